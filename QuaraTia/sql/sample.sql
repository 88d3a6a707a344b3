-- A few sample rows for schema.sql: two services in English (LanguageID2 = 1) and French (LanguageID2 = 2) and the
-- lookups they point to.
INSERT INTO TALLETRA_Setup_Nomenclature_HDR VALUES (1, 'DEFAULT', 'Default nomenclature', 1);
INSERT INTO TALLETRA_Setup_Nomenclature_HDR VALUES (2, 'DRATENIX', 'Dratenix nomenclature', 1);
INSERT INTO TALLETRA_Setup_Nomenclature_HDR VALUES (1, 'DEFAULT', 'Nomenclature par défaut', 2);
INSERT INTO TALLETRA_Setup_Nomenclature_HDR VALUES (2, 'DRATENIX', 'Nomenclature Dratenix', 2);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (1, 'External', 'Vendors only', 44, 1);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (2, 'Internal', 'Consultants only', 44, 1);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (3, 'Mixed', 'Vendors or consultants', 44, 1);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (1, 'Externe', 'Fournisseurs seulement', 44, 2);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (2, 'Interne', 'Consultants seulement', 44, 2);
INSERT INTO TALLETRA_Setup_DualID_Component VALUES (3, 'Mixte', 'Fournisseurs ou consultants', 44, 2);
INSERT INTO TALLETRA_Setup_TripleID_HDR VALUES (1, 'Medical report', 'Medical', 2, 1);
INSERT INTO TALLETRA_Setup_TripleID_HDR VALUES (2, 'Assessment report', 'Assessment', 2, 1);
INSERT INTO TALLETRA_Setup_TripleID_HDR VALUES (1, 'Rapport médical', 'Médical', 2, 2);
INSERT INTO TALLETRA_Setup_TripleID_HDR VALUES (2, 'Rapport d''évaluation', 'Évaluation', 2, 2);
INSERT INTO TALLETRA_Setup_TAT_HDR VALUES (1, 'Standard 30 days', '%REPORT within 30 days', 1);
INSERT INTO TALLETRA_Setup_TAT_HDR VALUES (2, 'Rush 5 days', '%REPORT within 5 days', 1);
INSERT INTO TALLETRA_Setup_TAT_HDR VALUES (1, 'Régulier 30 jours', '%REPORT en 30 jours', 2);
INSERT INTO TALLETRA_Setup_TAT_HDR VALUES (2, 'Urgent 5 jours', '%REPORT en 5 jours', 2);
INSERT INTO TALLETRA_Setup_Service_HDR VALUES (1, 'Vocational assessment', 'VA', 1);
INSERT INTO TALLETRA_Setup_Service_HDR VALUES (2, 'Disability management', 'DM', 1);
INSERT INTO TALLETRA_Setup_Service_HDR VALUES (1, 'Évaluation professionnelle', 'ÉP', 2);
INSERT INTO TALLETRA_Setup_Service_HDR VALUES (2, 'Gestion de l''invalidité', 'GI', 2);
INSERT INTO TALLETRA_Setup_Service_Detail VALUES (1, 'Vocational assessment', 1, 1, 1.5, 1200, 1, 3, 1, 1, 0, 0, 0, 1, 2, 1, 2, 1, 0, 1, 2500, 2, 0, 1, 0, 1, 7, 1);
INSERT INTO TALLETRA_Setup_Service_Detail VALUES (1, 'Évaluation professionnelle', 1, 1, 1.5, 1200, 1, 3, 1, 1, 0, 0, 0, 1, 2, 1, 2, 1, 0, 1, 2500, 2, 0, 1, 0, 1, 7, 2);
INSERT INTO TALLETRA_Setup_Service_Detail VALUES (2, 'Disability management', 1, 0, 2, 800, 2, 2, 0, 0, 1, 1, 1, 0, 1, NULL, NULL, 0, 1, 0, 0, 0, 1, 0, 1, 0, 8, 1);
INSERT INTO TALLETRA_Setup_Service_Detail VALUES (2, 'Gestion de l''invalidité', 1, 0, 2, 800, 2, 2, 0, 0, 1, 1, 1, 0, 1, NULL, NULL, 0, 1, 0, 0, 0, 1, 0, 1, 0, 8, 2);
